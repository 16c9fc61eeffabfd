// Stand-in for the backend: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--seed other.json]
Alnetor.Server.BackendServer.Create(args).Run();
